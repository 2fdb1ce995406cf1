#!/usr/bin/env bash
# Stand-in for the automation tool: the outside test tool (AutomationTool in a configuration) that executes
# ExecutionList.txt against the application under test. Run in the folder that holds ExecutionList.txt, it
# writes TestResultsSummary.txt there, first with every TestCase "Not Executed", then again after each test
# case with its result: "Failed" when one of its ...Verify... lines has a first data field that differs from
# its second, else "Passed". An action line <App>.Wait sleeps its first data field in seconds. Every line it
# executes is appended to the details log named by its first parameter, when one is given.
details_log="$1"
ids=(); descriptions=(); statuses=(); details=(); times=()

write_summary() {
	{
		printf 'Test Case ID\tDescription\tStatus\tComment\tDetails\tExecution Time\r\n'
		for i in "${!ids[@]}"; do
			printf '%s\t%s\t%s\t\t%s\t%s\r\n' "${ids[$i]}" "${descriptions[$i]}" "${statuses[$i]}" "${details[$i]}" "${times[$i]}"
		done
	} > TestResultsSummary.txt
}

finish_test_case() {
	if [ "$current" -ge 0 ]; then
		statuses[$current]=$([ -n "${details[$current]}" ] && echo Failed || echo Passed)
		times[$current]="0:00:$(printf '%02d' $((SECONDS - started)))"
		write_summary
	fi
}

# Fields are tab-separated and may be empty: read them split at \037 instead of tabs.
while IFS=$'\037' read -r keyword name id rest; do
	if [ "$keyword" = TestCase ]; then
		ids+=("$id"); descriptions+=("$name"); statuses+=("Not Executed"); details+=(""); times+=("")
	fi
done < <(tr '\t' '\037' < ExecutionList.txt | tr -d '\r')
write_summary

current=-1
while IFS= read -r line; do
	[ -n "$details_log" ] && printf '%s\n' "$line" >> "$details_log"
	IFS=$'\037' read -r command data1 data2 rest <<< "$(printf '%s' "$line" | tr '\t' '\037')"
	case "$command" in
		TestCase)
			finish_test_case
			current=$((current + 1)); started=$SECONDS ;;
		*.Verify*)
			if [ "$data1" != "$data2" ]; then
				details[$current]="${details[$current]:+${details[$current]} }$command failed: '$data1' differs from '$data2'."
			fi ;;
		*.Wait)
			sleep "$data1" ;;
	esac
done < <(tr -d '\r' < ExecutionList.txt)
finish_test_case
